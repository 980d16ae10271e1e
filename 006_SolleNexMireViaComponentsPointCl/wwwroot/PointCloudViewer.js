// The point-cloud viewer's WebGL side, on npm three (import map in the app's index.html). PointCloudViewerClientService
// calls the exports and gets the callbacks (OnPointsLoaded, OnFPS, OnPanoEnter/Exit, OnMeasureHitTest/Selected).
// Points: byte ranges of the blob "{end point}/{file id}/cloud.aic?{SAS}", 15 bytes a point: float32 x, y, z (little-endian)
// and the r, g, b bytes. Panoramas: "{end point}/{file id}/pano/{scan index}.bmp?{SAS}", equirectangular in the mapping
// of three's SphereGeometry. The data is Z up, the scene Y up: scene = (x, z, -y) less the cloud's centre.
import * as THREE from 'three';
import { OrbitControls } from 'three/addons/controls/OrbitControls.js';

const c_Assembly = 'Renrenex.Components.PointCloudViewer.Client';
const c_PointBytes = 15;
const c_Near = 0.05;

// kept while the page lives, so a viewer loaded again starts as the last one was left
const m_Settings = { pointSize: 35, pointLogSize: 3, panoOrbSize: 1, zoomToCursor: false, clipBetweenTarget: false, orbit: true, invertX: false, invertY: false };
let m_Viewer = null;

window.enterFullScreen = fun => document.getElementById(fun)?.requestFullscreen();
window.exitFullScreen = fun => document.fullscreenElement && document.exitFullscreen();

function callBack(name, ...args) {
    return DotNet.invokeMethodAsync(c_Assembly, name, ...args);
}

function toScene(x, y, z) {
    const l_Center = m_Viewer.center;
    return new THREE.Vector3(x - l_Center.x, z - l_Center.z, l_Center.y - y);
}

// back to the data, ordered (x, z, y) as the measurements show them
function toMeasure(point) {
    const l_Center = m_Viewer.center;
    return [point.x + l_Center.x, point.y + l_Center.z, l_Center.y - point.z];
}

export function CheckForMobileDevice() {
    return /Mobi|Android|iPhone|iPad/i.test(navigator.userAgent);
}

export function load(containerId, fileId, bearer, endPoint) {
    unload(containerId);
    const l_Container = document.getElementById(containerId);
    const l_Renderer = new THREE.WebGLRenderer();
    l_Renderer.outputColorSpace = THREE.LinearSRGBColorSpace;
    l_Renderer.localClippingEnabled = true;
    l_Renderer.setPixelRatio(window.devicePixelRatio);
    l_Container.appendChild(l_Renderer.domElement);

    const l_Camera = new THREE.PerspectiveCamera(60, 1, c_Near, 10000);
    const l_Controls = new OrbitControls(l_Camera, l_Renderer.domElement);
    const l_RotateLeft = l_Controls._rotateLeft.bind(l_Controls);
    const l_RotateUp = l_Controls._rotateUp.bind(l_Controls);
    l_Controls._rotateLeft = fun => l_RotateLeft(m_Settings.invertX ? -fun : fun);
    l_Controls._rotateUp = fun => l_RotateUp(m_Settings.invertY ? -fun : fun);
    l_Controls.zoomToCursor = m_Settings.zoomToCursor;

    const l_Scene = new THREE.Scene();
    l_Scene.background = new THREE.Color().setRGB(0x20 / 255, 0x26 / 255, 0x2e / 255, THREE.LinearSRGBColorSpace);
    m_Viewer = {
        container: l_Container, renderer: l_Renderer, camera: l_Camera, controls: l_Controls, scene: l_Scene, fileId, endPoint,
        center: new THREE.Vector3(), extent: 1, orbitDistance: 1,
        points: new THREE.Group(), orbs: new THREE.Group(), measure: new THREE.Group(),
        clipPlane: new THREE.Plane(new THREE.Vector3(0, -1, 0), 1e9),
        raycaster: new THREE.Raycaster(), measuring: 0, markers: [], line: null, pano: null,
        frames: 0, fpsTime: performance.now(), down: null, frame: 0
    };
    m_Viewer.material = new THREE.PointsMaterial({ vertexColors: true, sizeAttenuation: false, clippingPlanes: [m_Viewer.clipPlane] });
    setPointSize(m_Settings.pointSize);
    l_Scene.add(m_Viewer.points, m_Viewer.orbs, m_Viewer.measure);

    m_Viewer.resizer = new ResizeObserver(resize);
    m_Viewer.resizer.observe(l_Container);
    l_Renderer.domElement.addEventListener('pointerdown', fun => m_Viewer.down = { x: fun.clientX, y: fun.clientY });
    l_Renderer.domElement.addEventListener('pointerup', onPointerUp);
    l_Renderer.domElement.addEventListener('pointermove', onPointerMove);
    animate();
}

export function unload(containerId) {
    if (!m_Viewer) {
        return;
    }
    cancelAnimationFrame(m_Viewer.frame);
    m_Viewer.resizer.disconnect();
    m_Viewer.controls.dispose();
    m_Viewer.renderer.dispose();
    m_Viewer.renderer.domElement.remove();
    m_Viewer = null;
}

export function modelLoaded() {
    resize();
}

function resize() {
    const l_Width = m_Viewer.container.clientWidth, l_Height = m_Viewer.container.clientHeight;
    if (l_Width && l_Height) {
        m_Viewer.renderer.setSize(l_Width, l_Height);
        m_Viewer.camera.aspect = l_Width / l_Height;
        m_Viewer.camera.updateProjectionMatrix();
    }
}

function animate() {
    m_Viewer.frame = requestAnimationFrame(animate);
    const l_Camera = m_Viewer.camera;
    m_Viewer.controls.update();
    // see through to the target: nothing nearer than the target is drawn
    l_Camera.near = m_Settings.clipBetweenTarget && !m_Viewer.pano
        ? Math.max(c_Near, l_Camera.position.distanceTo(m_Viewer.controls.target) * 0.95) : c_Near;
    l_Camera.updateProjectionMatrix();
    m_Viewer.renderer.render(m_Viewer.scene, l_Camera);

    m_Viewer.frames++;
    const l_Now = performance.now();
    if (l_Now - m_Viewer.fpsTime >= 1000) {
        callBack('OnFPS', m_Viewer.frames * 1000 / (l_Now - m_Viewer.fpsTime));
        m_Viewer.frames = 0;
        m_Viewer.fpsTime = l_Now;
    }
}

export function setView(minX, maxX, minY, maxY, minZ, maxZ, totalPoints) {
    m_Viewer.center.set((minX + maxX) / 2, (minY + maxY) / 2, minZ);
    m_Viewer.extent = Math.max(maxX - minX, maxY - minY, maxZ - minZ, 1e-3);
    m_Viewer.raycaster.params.Points.threshold = m_Viewer.extent / 150;
    m_Viewer.camera.position.copy(toScene((minX + maxX) / 2, minY - (maxY - minY) * 0.6, maxZ + m_Viewer.extent * 0.6));
    m_Viewer.controls.target.copy(toScene((minX + maxX) / 2, (minY + maxY) / 2, minZ));
    m_Viewer.orbitDistance = m_Viewer.camera.position.distanceTo(m_Viewer.controls.target);
    if (!m_Settings.orbit) {
        setOrbitLook(false);
    }
}

// the plan of the site (the cloud seen from above) under the cloud
export function setSitePlan(fileId, width, height, minX, minY, minZ) {
    const l_Plan = new THREE.Mesh(new THREE.PlaneGeometry(width, height),
        new THREE.MeshBasicMaterial({ map: new THREE.TextureLoader().load(`api/pointcloud/thumb/${fileId}`) }));
    l_Plan.rotation.x = -Math.PI / 2;
    l_Plan.position.copy(toScene(minX + width / 2, minY + height / 2, minZ - m_Viewer.extent / 500));
    m_Viewer.scene.add(l_Plan);
}

export function addScanPositions(json, sas) {
    for (const l_Scan of JSON.parse(json)) {
        const l_Orb = new THREE.Mesh(new THREE.SphereGeometry(m_Viewer.extent / 80, 24, 12), new THREE.MeshBasicMaterial({ color: 0xff8800 }));
        l_Orb.position.copy(toScene(l_Scan.TranslationX, l_Scan.TranslationY, l_Scan.TranslationZ));
        l_Orb.quaternion.set(l_Scan.RotationX, l_Scan.RotationZ, -l_Scan.RotationY, l_Scan.RotationW);
        l_Orb.scale.setScalar(m_Settings.panoOrbSize);
        l_Orb.userData.url = `${m_Viewer.endPoint}/${m_Viewer.fileId}/pano/${l_Scan.Index}.bmp?${sas}`;
        m_Viewer.orbs.add(l_Orb);
    }
}

export async function addPoints(fileId, offset, length, sas) {
    const l_Viewer = m_Viewer;
    const l_Response = await fetch(`${l_Viewer.endPoint}/${fileId}/cloud.aic?${sas}`, { headers: { Range: `bytes=${offset}-${offset + length - 1}` } });
    if (!l_Response.ok) {
        throw new Error(`the points could not be read (${l_Response.status})`);
    }
    const l_Data = new DataView(await l_Response.arrayBuffer());
    const l_Count = Math.floor(l_Data.byteLength / c_PointBytes);
    const l_Positions = new Float32Array(l_Count * 3), l_Colors = new Float32Array(l_Count * 3);
    for (let i = 0; i < l_Count; i++) {
        const l_At = i * c_PointBytes;
        const l_Point = toScene(l_Data.getFloat32(l_At, true), l_Data.getFloat32(l_At + 4, true), l_Data.getFloat32(l_At + 8, true));
        l_Point.toArray(l_Positions, i * 3);
        l_Colors.set([l_Data.getUint8(l_At + 12) / 255, l_Data.getUint8(l_At + 13) / 255, l_Data.getUint8(l_At + 14) / 255], i * 3);
    }
    if (l_Viewer === m_Viewer) {
        addGeometry(l_Positions, l_Colors);
        await callBack('OnPointsLoaded', l_Data.byteLength);
    }
}

function addGeometry(positions, colors) {
    const l_Geometry = new THREE.BufferGeometry();
    l_Geometry.setAttribute('position', new THREE.BufferAttribute(positions, 3));
    l_Geometry.setAttribute('color', new THREE.BufferAttribute(colors, 3));
    m_Viewer.points.add(new THREE.Points(l_Geometry, m_Viewer.material));
}

// degrade the density: every other point stays
export function reducePoints() {
    for (const l_Points of [...m_Viewer.points.children]) {
        const l_Positions = l_Points.geometry.attributes.position.array, l_Colors = l_Points.geometry.attributes.color.array;
        const l_Keep = l_Positions.length / 3 >> 1;
        const l_NewPositions = new Float32Array(l_Keep * 3), l_NewColors = new Float32Array(l_Keep * 3);
        for (let i = 0; i < l_Keep; i++) {
            l_NewPositions.set(l_Positions.subarray(i * 6, i * 6 + 3), i * 3);
            l_NewColors.set(l_Colors.subarray(i * 6, i * 6 + 3), i * 3);
        }
        l_Points.geometry.dispose();
        m_Viewer.points.remove(l_Points);
        addGeometry(l_NewPositions, l_NewColors);
    }
}

export function setPointSize(size) {
    m_Settings.pointSize = size;
    m_Viewer.material.size = size / 10 * m_Settings.pointLogSize / 3;
}

export function setPointLogSize(size) {
    m_Settings.pointLogSize = size;
    setPointSize(m_Settings.pointSize);
}

export function setPanoOrbSize(size) {
    m_Settings.panoOrbSize = size;
    m_Viewer.orbs.children.forEach(fun => fun.scale.setScalar(size));
}

// the cloud above this height (of the data) is cut away
export function setZClip(z) {
    m_Viewer.clipPlane.constant = z - m_Viewer.center.z;
}

export function setZoomToCursor(value) {
    m_Settings.zoomToCursor = m_Viewer.controls.zoomToCursor = value;
}

export function getZoomToCursor() {
    return m_Settings.zoomToCursor;
}

export function setClipBetweenTarget(value) {
    m_Settings.clipBetweenTarget = value;
}

export function getClipBetweenTarget() {
    return m_Settings.clipBetweenTarget;
}

// orbit around a target, or look around from where the camera stands (the target just in front of it)
export function setOrbitLook(isOrbit) {
    m_Settings.orbit = isOrbit;
    const l_Camera = m_Viewer.camera, l_Controls = m_Viewer.controls;
    const l_Direction = l_Controls.target.clone().sub(l_Camera.position).normalize();
    if (!isOrbit) {
        m_Viewer.orbitDistance = l_Camera.position.distanceTo(l_Controls.target);
    }
    l_Controls.target.copy(l_Camera.position).addScaledVector(l_Direction, isOrbit ? m_Viewer.orbitDistance : 0.01);
    l_Controls.enableZoom = isOrbit;
}

export function getOrbitLook() {
    return m_Settings.orbit;
}

export function setInvertX(value) {
    m_Settings.invertX = value;
}

export function getInvertX() {
    return m_Settings.invertX;
}

export function setInvertY(value) {
    m_Settings.invertY = value;
}

export function getInvertY() {
    return m_Settings.invertY;
}

export function setCameraPosition(position, weight) {
    m_Viewer.camera.position.lerp(toScene(position.x, position.y, position.z), weight);
}

function pick(event, objects) {
    const l_Rect = m_Viewer.renderer.domElement.getBoundingClientRect();
    const l_Pointer = new THREE.Vector2((event.clientX - l_Rect.left) / l_Rect.width * 2 - 1, -(event.clientY - l_Rect.top) / l_Rect.height * 2 + 1);
    m_Viewer.raycaster.setFromCamera(l_Pointer, m_Viewer.camera);
    return m_Viewer.raycaster.intersectObjects(objects.children, false)[0];
}

// the cloud point nearest the camera within the pick threshold of the pointer's ray
function pickPoint(event) {
    const l_Hit = pick(event, m_Viewer.points);
    return l_Hit && new THREE.Vector3().fromBufferAttribute(l_Hit.object.geometry.attributes.position, l_Hit.index);
}

function onPointerMove(event) {
    if (!m_Viewer.measuring) {
        return;
    }
    const l_Point = pickPoint(event);
    if (l_Point) {
        setMarker(m_Viewer.measuring, l_Point);
        callBack('OnMeasureHitTest', ...toMeasure(l_Point));
    }
}

// a click (no drag): picks a measure point, or enters the panorama of the scan orb under the pointer
function onPointerUp(event) {
    const l_Down = m_Viewer.down;
    if (!l_Down || Math.abs(event.clientX - l_Down.x) + Math.abs(event.clientY - l_Down.y) > 4) {
        return;
    }
    if (m_Viewer.measuring) {
        const l_Point = pickPoint(event);
        if (l_Point) {
            setMarker(m_Viewer.measuring, l_Point);
            m_Viewer.measuring = 0;
            callBack('OnMeasureSelected', ...toMeasure(l_Point));
        }
    } else if (!m_Viewer.pano) {
        const l_Orb = pick(event, m_Viewer.orbs)?.object;
        if (l_Orb) {
            enterPano(l_Orb);
        }
    }
}

export function takeMeasurement(pointIndex) {
    m_Viewer.measuring = pointIndex;
}

function setMarker(pointIndex, point) {
    let l_Marker = m_Viewer.markers[pointIndex - 1];
    if (!l_Marker) {
        l_Marker = m_Viewer.markers[pointIndex - 1] = new THREE.Mesh(new THREE.SphereGeometry(m_Viewer.extent / 300),
            new THREE.MeshBasicMaterial({ color: pointIndex === 1 ? 0x00ff66 : 0xff3355, depthTest: false }));
        m_Viewer.measure.add(l_Marker);
    }
    l_Marker.position.copy(point);
    if (m_Viewer.markers[0] && m_Viewer.markers[1]) {
        if (!m_Viewer.line) {
            m_Viewer.line = new THREE.Line(new THREE.BufferGeometry(), new THREE.LineBasicMaterial({ color: 0xffff00, depthTest: false }));
            m_Viewer.measure.add(m_Viewer.line);
        }
        m_Viewer.line.geometry.setFromPoints([m_Viewer.markers[0].position, m_Viewer.markers[1].position]);
    }
}

// the measurement stays in the scene (until the viewer is unloaded); the next one starts anew
export function finishMeasurement() {
    m_Viewer.measuring = 0;
    m_Viewer.markers = [];
    m_Viewer.line = null;
}

export function cancelMeasurement() {
    m_Viewer.measuring = 0;
    for (const l_Object of [...m_Viewer.markers, m_Viewer.line]) {
        l_Object?.removeFromParent();
    }
    m_Viewer.markers = [];
    m_Viewer.line = null;
}

function enterPano(orb) {
    const l_Camera = m_Viewer.camera, l_Controls = m_Viewer.controls;
    const l_Texture = new THREE.TextureLoader().load(orb.userData.url);
    const l_Sphere = new THREE.Mesh(new THREE.SphereGeometry(m_Viewer.extent, 64, 32), new THREE.MeshBasicMaterial({ map: l_Texture, side: THREE.BackSide }));
    l_Sphere.position.copy(orb.position);
    l_Sphere.quaternion.copy(orb.quaternion);
    m_Viewer.pano = { sphere: l_Sphere, position: l_Camera.position.clone(), target: l_Controls.target.clone(), zoom: l_Controls.enableZoom };
    m_Viewer.scene.add(l_Sphere);
    m_Viewer.points.visible = m_Viewer.orbs.visible = m_Viewer.measure.visible = false;
    const l_Direction = l_Controls.target.clone().sub(l_Camera.position).setY(0).normalize();
    l_Camera.position.copy(orb.position);
    l_Controls.target.copy(orb.position).addScaledVector(l_Direction, 0.01);
    l_Controls.enableZoom = l_Controls.enablePan = false;
    callBack('OnPanoEnter');
}

export function leavePanoView() {
    const l_Pano = m_Viewer.pano;
    if (!l_Pano) {
        return;
    }
    l_Pano.sphere.removeFromParent();
    l_Pano.sphere.material.map.dispose();
    l_Pano.sphere.geometry.dispose();
    m_Viewer.camera.position.copy(l_Pano.position);
    m_Viewer.controls.target.copy(l_Pano.target);
    m_Viewer.controls.enableZoom = l_Pano.zoom;
    m_Viewer.controls.enablePan = true;
    m_Viewer.points.visible = m_Viewer.orbs.visible = m_Viewer.measure.visible = true;
    m_Viewer.pano = null;
    callBack('OnPanoExit');
}
